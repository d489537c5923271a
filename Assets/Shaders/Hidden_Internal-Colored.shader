Shader "Hidden/Internal-Colored" {}
