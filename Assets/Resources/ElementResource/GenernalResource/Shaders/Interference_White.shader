Shader "Interference/White" {}
