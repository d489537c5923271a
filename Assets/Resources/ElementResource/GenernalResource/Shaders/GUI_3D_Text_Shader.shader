Shader "GUI/3D Text Shader" {}
